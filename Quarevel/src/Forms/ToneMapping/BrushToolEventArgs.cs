using System;

namespace Quarevel.Forms.ToneMapping
{
    /// <summary>
    /// What a change of the brush and lasso selections left: whether the current selection is
    /// empty, whether its remaining strokes were made in the current adjustment mode (so they can
    /// be undone), whether only the blending settings need rendering again, and whether the
    /// change came from the brush (not the lasso).
    /// </summary>
    public class BrushToolEventArgs : EventArgs
    {
        public BrushToolEventArgs(bool isSelectionEmpty, bool sameAdjustmentType, bool needsOnlyBlending, bool isSelectionBrush)
        {
            IsSelectionEmpty = isSelectionEmpty;
            SameAdjustmentType = sameAdjustmentType;
            NeedsOnlyBlending = needsOnlyBlending;
            IsSelectionBrush = isSelectionBrush;
        }

        public bool IsSelectionEmpty { get; private set; }

        public bool SameAdjustmentType { get; private set; }

        public bool NeedsOnlyBlending { get; private set; }

        public bool IsSelectionBrush { get; private set; }
    }
}
