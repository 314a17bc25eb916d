namespace Quarevel.Misc.Exceptions
{
    /// <summary>
    /// A processing run stopped because memory ran out.
    /// </summary>
    public class OutOfMemoryProcessException : QuarevelException
    {
        public OutOfMemoryProcessException(string message) : base(message) { }
    }
}
