namespace Quarevel.Misc.Exceptions
{
    /// <summary>
    /// The HDR merge ran out of memory while removing ghosts.
    /// </summary>
    public class OutOfMemoryHdrGenerationDeghost : OutOfMemoryProcessException
    {
        public OutOfMemoryHdrGenerationDeghost() : base(LocalText.TextMsgOutOfMemory) { }
    }
}
