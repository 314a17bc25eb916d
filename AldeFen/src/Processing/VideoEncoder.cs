/*
 * Holds the settings for encoding a list of image files as a video: frame size, frame rate, output
 * file name and a compression flag. Both constructors set the base flags isIntegre and
 * doLoadImages=false. The longer constructor then stores the values and wraps each file name in a
 * PhotoImage through SetInputImages. ProcessPhoto has an empty body.
 */
using System.Drawing;

namespace AldeFen.Processing
{
    public class VideoEncoder : PhotoProcessor
    {
        #region Fields
        private Size encSize;
		private double fps;
		string videoFilename;
		private bool compress;
		#endregion

		#region Constructor

		public VideoEncoder()
		{
			isIntegre = true;
			doLoadImages = false;
		}
		/// <summary>
		/// Chains to the parameterless constructor, so the base flags are set before the input
		/// photos are assigned.
		/// </summary>
		public VideoEncoder(string[] inputFileNames, Size encSize, double fps, string videoFilename):this()
		{
            this.videoFilename = videoFilename;
            this.fps = fps;
            this.encSize = encSize;
			SetInputImages(inputFileNames);
		}
		public void SetInputImages(string[] inputFileNames)
		{
			// Makes one PhotoImage per file name, in the same order, and replaces any earlier
			// InputPhotos.
			PhotoImage[] list = new PhotoImage[inputFileNames.Length];
			for(int i = 0; i < inputFileNames.Length; i++)
				list[i] = new PhotoImage(inputFileNames[i],false);
			InputPhotos = list;
		}
		#endregion
		#region Properties
		public Size OutputMovieSize
		{
			get { return encSize; }
			set { encSize = value; }
		}
		public double FramesPerSecond
		{
			get { return fps; }
			set { fps = value; }
		}
		public string OutputFileName
		{
			get { return videoFilename; }
			set { videoFilename = value; }
		}
		public bool CompressStream
		{
			get { return compress; }
			set { compress = value; }
		}
		#endregion

		#region Methods
		protected override void ProcessPhoto()
		{}
		#endregion
	}
}
