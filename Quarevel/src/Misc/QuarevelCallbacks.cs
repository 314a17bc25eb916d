namespace Quarevel.Misc
{
    /// <summary>
    /// Callbacks the image engine calls while it works.
    /// </summary>
    public static class QuarevelCallbacks
    {
        /// <summary>Progress from 0 to 100; setting cancel to non-zero asks the engine to stop.</summary>
        public delegate void ProgressCallback(float progress, ref int cancel);
    }
}
