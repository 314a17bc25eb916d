using AldeFen;
using AldeFen.Processing.Settings;

namespace AldeFen.Processing
{
    /// <summary>
    /// The process that loads the photos chosen to merge: a run loads them (PhotoProcessor's
    /// loading step), and the loaded photos are its output.
    /// </summary>
    public class ImageLoader : PhotoProcessor
    {
        /// <summary>
        /// The photos are thumbnails of the files, for their exposures to be guessed or entered.
        /// </summary>
        public bool isThumbnail;

        public ImageLoader()
        {
            Name = "ImageLoader";
            settings = new XmpSettings();
        }

        /// <summary>
        /// The input photos, unless outputs were set.
        /// </summary>
        public override PhotoImage[] OutputPhotos
        {
            get { return base.OutputPhotos ?? InputPhotos; }
            set { base.OutputPhotos = value; }
        }

        /// <summary>
        /// The run has loaded the input photos before this is called, and loading is all this
        /// process does.
        /// </summary>
        protected override void ProcessPhoto()
        {
        }
    }
}
