using System;

namespace Quarevel.Forms.ToneMapping
{
    /// <summary>
    /// The brush of the brush tool window: size in preview pixels, round or square tip, opacity
    /// (0 to 1), softness of its edge and edge sensitivity (0 to 100), and whether it stops at
    /// edges (AutoMask).
    /// </summary>
    public class BrushArgs : EventArgs
    {
        public BrushArgs(int size, bool isRound, float opacity, float softness, float sensitivity, bool autoMask)
        {
            Size = size;
            IsRound = isRound;
            Opacity = opacity;
            Softness = softness;
            Sensitivity = sensitivity;
            AutoMask = autoMask;
        }

        public int Size { get; private set; }

        public bool IsRound { get; private set; }

        public float Opacity { get; private set; }

        public float Softness { get; private set; }

        public float Sensitivity { get; private set; }

        public bool AutoMask { get; private set; }
    }
}
