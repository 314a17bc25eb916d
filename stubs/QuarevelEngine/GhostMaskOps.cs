// Stand-in for the native image libraries: the ghost mask files of selective de-ghosting. A mask
// file holds the view size its paths were drawn on and, for each path, the photo it is taken from
// and its points: little-endian 32-bit integers, view width, view height, path count, then per
// path its photo index, point count and x, y of each point.
using System;
using System.IO;
using static Quarevel.Engine.ProcessingPixels;

namespace Quarevel.Engine
{
    public static class GhostMaskOps
    {
        /// <summary>
        /// write_ghost_mask(filename, viewWidth, viewHeight, numberOfPaths, indexPhotoForPath,
        /// nbPointsForPath, pointsCoordForPath): returns the number of points written, -1 when
        /// the file cannot be written.
        /// </summary>
        public static object write_ghost_mask(object[] args)
        {
            int paths = Int(args[3]);
            int[] photos = (int[])args[4], pointCounts = (int[])args[5], coordinates = (int[])args[6];
            try
            {
                using (BinaryWriter writer = new BinaryWriter(File.Create((string)args[0])))
                {
                    writer.Write(Int(args[1]));
                    writer.Write(Int(args[2]));
                    writer.Write(paths);
                    int points = 0;
                    for (int p = 0; p < paths; p++)
                    {
                        writer.Write(photos[p]);
                        writer.Write(pointCounts[p]);
                        for (int i = 0; i < pointCounts[p] * 2; i++)
                            writer.Write(coordinates[points * 2 + i]);
                        points += pointCounts[p];
                    }
                    return points;
                }
            }
            catch (IOException)
            {
                return -1;
            }
        }

        /// <summary>
        /// get_mask_info(filename, viewWidth[1], viewHeight[1], nbPaths[1]): returns the number of
        /// points of all paths, -1 when the file is not a mask file.
        /// </summary>
        public static object get_mask_info(object[] args)
        {
            return ReadMask((string)args[0], (int[])args[1], (int[])args[2], (int[])args[3], null, null, null);
        }

        /// <summary>
        /// get_mask_data(filename, indexPhotoForPath, nbPointsForPath, pointsCoordForPath): fills
        /// the arrays sized from get_mask_info; returns the number of points, -1 on failure.
        /// </summary>
        public static object get_mask_data(object[] args)
        {
            return ReadMask((string)args[0], new int[1], new int[1], new int[1], (int[])args[1], (int[])args[2], (int[])args[3]);
        }

        private static int ReadMask(string fileName, int[] viewWidth, int[] viewHeight, int[] pathCount, int[] photos, int[] pointCounts, int[] coordinates)
        {
            try
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
                {
                    viewWidth[0] = reader.ReadInt32();
                    viewHeight[0] = reader.ReadInt32();
                    pathCount[0] = reader.ReadInt32();
                    if (viewWidth[0] <= 0 || viewHeight[0] <= 0 || pathCount[0] < 0)
                        return -1;
                    int points = 0;
                    for (int p = 0; p < pathCount[0]; p++)
                    {
                        int photo = reader.ReadInt32(), count = reader.ReadInt32();
                        if (count < 0)
                            return -1;
                        if (photos != null)
                        {
                            photos[p] = photo;
                            pointCounts[p] = count;
                        }
                        for (int i = 0; i < count * 2; i++)
                        {
                            int value = reader.ReadInt32();
                            if (coordinates != null)
                                coordinates[points * 2 + i] = value;
                        }
                        points += count;
                    }
                    return points;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return -1;
            }
        }
    }
}
