namespace Quarevel.Misc.Exceptions
{
    /// <summary>
    /// A file whose type the program does not read.
    /// </summary>
    public class UknownFileTypeException : QuarevelException
    {
        public UknownFileTypeException(string message) : base(message) { }
    }
}
