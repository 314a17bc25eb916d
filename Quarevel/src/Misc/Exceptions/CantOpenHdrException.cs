namespace Quarevel.Misc.Exceptions
{
    /// <summary>
    /// An HDR file that could not be read, with the engine's code and the step that failed.
    /// </summary>
    public class CantOpenHdrException : QuarevelException
    {
        public enum ExceptionLocation
        {
            ExceptionLocationInvalidFormat,
            ExceptionLocationPixelDimensions,
        }

        public int ErrorCode { get; private set; }
        public ExceptionLocation Location { get; private set; }

        public CantOpenHdrException(int errorCode, ExceptionLocation location)
            : base(string.Format("Cannot open the HDR image ({0}, error {1}).", location, errorCode))
        {
            ErrorCode = errorCode;
            Location = location;
        }
    }
}
