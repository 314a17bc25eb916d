using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO;

namespace AldeFen
{
    /// <summary>
    /// Find sets of bracketed photos
    /// </summary>
    public class BracketedSetFinder
    {
        /// <summary>
        /// Two exposures closer than this many log2 steps (a fifth of a stop) count as the same
        /// bracket step, so a repeat of one step starts a new set.
        /// </summary>
        private double minLog2Diff = 0.2;
        private int minImages;
        private int maxImages;
        private bool allowEvenSets;
        private double maxTimeDifference;
        /// <summary>
        /// Only the five-argument constructor sets this; the four-argument form passes the same
        /// value for RAW and non-RAW files.
        /// </summary>
        private double maxTimeDifferenceRAW = 0.0;

        /// <summary>
        /// Constructor using the same max. time difference for RAW and non-RAW files
        /// </summary>
        /// <param name="maxTimeDifference">See maxTimeDifference field</param>
        /// <param name="minImages">See minImages field</param>
        /// <param name="maxImages">See maxImages field</param>
        /// <param name="allowEvenSets">See allowEvenSets field</param>
        /// <param name="searchCriteria">Unused</param>
        public BracketedSetFinder(double maxTimeDifference, int minImages, int maxImages, bool allowEvenSets, Predicate<FileInfo> searchCriteria)
            : this(maxTimeDifference, maxTimeDifference, minImages, maxImages, allowEvenSets)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="maxTimeDifference">Max. allowed difference (in seconds) between two successive photos</param>
        /// <param name="maxTimeDifferenceRAW">Max. allowed difference (in seconds) between two successive RAW photos</param>
        /// <param name="minImages">Minimum allowed number of images per set</param>
        /// <param name="maxImages">Maximum allowed number of images per set</param>
        /// <param name="allowEvenSets">Whether to allow even-sized sets</param>
        public BracketedSetFinder(double maxTimeDifference, double maxTimeDifferenceRAW, int minImages, int maxImages, bool allowEvenSets)
        {
            this.maxTimeDifference = maxTimeDifference;
            this.maxTimeDifferenceRAW = maxTimeDifferenceRAW;
            this.minImages = minImages;
            this.maxImages = maxImages;
            this.allowEvenSets = allowEvenSets;
        }

        private static string ToString(int[] arr)
        {
            StringBuilder str = new StringBuilder();

            str.Append("[");
            bool first = true;

            foreach (int i in arr)
            {
                if (!first)
                    str.Append(",");
                else
                    first = false;

                str.Append(i);
            }

            str.Append("]");

            return str.ToString();
        }

        /// <summary>
        /// A run counts as a set only if its size is within [minImages, maxImages] and, unless even
        /// sets are allowed, odd; with 3..7 and no even sets, 3, 5 and 7 pass while 4 and 6 are
        /// dropped.
        /// </summary>
        private bool IsBracketedSet(ArrayList set)
        {
            if (set.Count < minImages || set.Count > maxImages)
                return false;
            else if ((set.Count % 2 == 0) && (!allowEvenSets))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Linear scan of the current run; sets are capped at maxImages, so the cost stays small.
        /// </summary>
        private bool ContainsLog2Exposure(ArrayList set, double log2Exposure)
        {
            foreach (PhotoImage pi in set)
            {
                if (Math.Abs(pi.Info.ExifInfo.Log2ExposureValue - log2Exposure) < minLog2Diff)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// <see cref="AldeFen.BracketedSetFinder.GetSets(IEnumerable&lt;FileInfo&gt;)"/>
        /// </summary>
        /// <param name="images">An enumerable collection of PhotoImage objects</param>
        /// <returns>A two-dimensional array of PhotoImage</returns>
        public PhotoImage[][] GetSets(IEnumerable<PhotoImage> images)
        {
            ArrayList tmpSet = new ArrayList();
            ArrayList fullSet = new ArrayList();
            TimeSpan totalReadTime = new TimeSpan(0, 0, 0);
            TimeSpan totalSortTime = new TimeSpan(0, 0, 0);

            // Images must arrive in capture order, because a set is cut whenever one of the time,
            // size, format or exposure rules breaks between neighbours.
            foreach (PhotoImage img in images)
            {
                DateTime start = DateTime.Now;
                // Null marks a file that failed to load; it is skipped, so it does not split a
                // run.
                if (img == null)
                {
                    continue;
                }

                Quarevel.Utils.MiscUtils.TraceMsg("Finding set on {0}", img.FileName);
                Quarevel.Utils.MiscUtils.TraceMsg("***Elapsed for read image: {0}", (DateTime.Now - start).TotalMilliseconds / 1000.0f);
                totalReadTime += (DateTime.Now - start);

                start = DateTime.Now;
                if (img.ImageFormat != Quarevel.Misc.EImageFormatType.FIF_UNKNOWN && img.ExifBuffer != null)
                {
                    ExifInfo info = img.Info.ExifInfo;
                    Quarevel.Utils.MiscUtils.TraceMsg("-- {0}: {1}", img.ShortFileName, info);

                    // Shots without exposure, aperture or a capture time cannot be placed in a
                    // bracket and are left out of every set.
                    if (info.Exposure > 0.0 && !double.IsInfinity(info.Exposure) && info.Aperture > 0.0 && info.Timestamp != ExifInfo.MissingDateTime)
                    {
                        if (tmpSet.Count > 0)
                        {
                            PhotoImage lastImage = (PhotoImage)tmpSet[tmpSet.Count - 1];
                            DateTime lastTime = lastImage.Info.ExifInfo.Timestamp;
                            // The gap is measured from the moment this shutter opened, found by
                            // taking the exposure time off its stamp. A 2 s shot stamped 10:00:05
                            // after one stamped 10:00:04 gives a gap of -1 s, which Math.Abs turns
                            // into 1 s.
                            DateTime thisTime = info.Timestamp.AddSeconds(-info.Exposure);
                            TimeSpan delta = thisTime.Subtract(lastTime);
                            Quarevel.Utils.MiscUtils.TraceMsg("-- Time from last one: {0}", delta.TotalSeconds);

                            // The limit used is chosen by whether the incoming image is RAW, not
                            // the previous one.
                            double usedMaxTime =
                                img.IsRaw ? maxTimeDifferenceRAW : maxTimeDifference;

                            if (Math.Abs(delta.TotalSeconds) > usedMaxTime ||
                                tmpSet.Count >= maxImages ||
                                lastImage.ImageFormat != img.ImageFormat ||
                                ContainsLog2Exposure(tmpSet, info.Log2ExposureValue))
                            {
                                Quarevel.Utils.MiscUtils.TraceMsg("-- End of set.  Reason:");

                                // This branch only picks the trace message; it uses the non-RAW
                                // limit and no Math.Abs, so a RAW or negative gap can end the set
                                // yet be logged under a later reason.
                                if (delta.TotalSeconds > maxTimeDifference)
                                {
                                    Quarevel.Utils.MiscUtils.TraceMsg("-- Time between photos too long: {0}", delta.TotalSeconds);
                                }
                                else if (tmpSet.Count >= maxImages)
                                {
                                    Quarevel.Utils.MiscUtils.TraceMsg("-- Too many photos in set: already have {0}", tmpSet.Count);
                                }
                                else if (lastImage.ImageFormat != img.ImageFormat)
                                {
                                    Quarevel.Utils.MiscUtils.TraceMsg("-- Format switch: old format: {0}, new format: {1}", lastImage.ImageFormat, img.ImageFormat);
                                }
                                else
                                {
                                    Quarevel.Utils.MiscUtils.TraceMsg("-- Set already contains log2 exposure similar to {0}", info.Log2ExposureValue);
                                }

                                /// "flush" the existing tmp set to a sorted set
                                if (IsBracketedSet(tmpSet))
                                {
                                    fullSet.Add(tmpSet.ToArray(typeof(PhotoImage)));
                                    Quarevel.Utils.MiscUtils.TraceMsg("-- Adding set of length " + tmpSet.Count);
                                }
                                else
                                {
                                    Quarevel.Utils.MiscUtils.TraceMsg("-- Set length {0}: Not a set.", tmpSet.Count);
                                }

                                // The run is cleared whether or not it made a set, and the image
                                // that broke it then starts the next run.
                                tmpSet.Clear();
                            }
                        }

                        tmpSet.Add(img);
                    }
                }

                Quarevel.Utils.MiscUtils.TraceMsg("***Elapsed for sorting: {0}", (DateTime.Now - start).TotalMilliseconds / 1000.0f);
                totalSortTime += (DateTime.Now - start);
            }

            Quarevel.Utils.MiscUtils.TraceMsg("***Total Elapsed reading image : {0}\n***Total Elapsed sorting : {1}\n",
                totalReadTime.TotalMilliseconds / 1000.0f,
                totalSortTime.TotalMilliseconds / 1000.0f);

            // handle the last set -- it may not have ended yet
            if (IsBracketedSet(tmpSet))
            {
                fullSet.Add(tmpSet.ToArray(typeof(PhotoImage)));
                Quarevel.Utils.MiscUtils.TraceMsg("-- Adding set of length " + tmpSet.Count);
            }

            return (PhotoImage[][])fullSet.ToArray(typeof(PhotoImage[]));
        }

        /// <summary>
        /// Given a collection of files, we'll return two-dimensional array of PhotoImages containing all of
        /// the bracketed sets found within the files.
        /// </summary>
        /// <remarks>
        /// This routine reads the Exif data out of all the files in the given collection in the given order.
        /// Then it does a search for sets.
        /// </remarks>
        /// <param name="files">An enumerable collection of FileInfo objects</param>
        /// <returns>A two-dimensional array of PhotoImage</returns>
        public PhotoImage[][] GetSets(IEnumerable<FileInfo> files)
        {
            ArrayList images = new ArrayList();

            foreach (FileInfo fi in files)
            {
                try
                {
                    PhotoImage img = new PhotoImage(fi.FullName, false);
                    images.Add(img);
                }
                catch (Exception)
                {
                    // Failed loads are kept as null so the overload above can skip them while
                    // keeping file order.
                    images.Add(null);
                }

            }

            return GetSets((PhotoImage[])images.ToArray(typeof(PhotoImage)));
        }
    }
}
