using System;

namespace Quarevel.Forms.ToneMapping
{
    /// <summary>
    /// The lasso of the brush tool window: Mode 0 places the outline point by point, 1 draws it
    /// freehand; Softness (preview pixels) feathers its edge; points within Distance of an edge
    /// of the magnet mask, whose contrast level is Contrast (EMagnetContrast), snap to it.
    /// </summary>
    public class LassoArgs : EventArgs
    {
        public const int ModePolygon = 0;

        public const int ModeFreehand = 1;

        public LassoArgs(int mode, int softness, int distance, int contrast)
        {
            Mode = mode;
            Softness = softness;
            Distance = distance;
            Contrast = contrast;
        }

        public int Mode { get; private set; }

        public int Softness { get; private set; }

        public int Distance { get; private set; }

        public int Contrast { get; private set; }
    }
}
