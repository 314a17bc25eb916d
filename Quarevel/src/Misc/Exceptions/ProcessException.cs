namespace Quarevel.Misc.Exceptions
{
    /// <summary>
    /// The image engine answered an operation with an error code.
    /// </summary>
    public class ProcessException : QuarevelException
    {
        public int ErrorCode { get; private set; }

        public ProcessException(int errorCode) : base(string.Format("Image processing failed with error {0}.", errorCode))
        {
            ErrorCode = errorCode;
        }
    }
}
