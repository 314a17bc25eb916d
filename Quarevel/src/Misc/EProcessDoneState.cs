/*
 * Three outcomes numbered 0 to 2, each under several names. A test for Cancelled also matches
 * Aborted or Stopped, since aliases share a value.
 */
namespace Quarevel.Misc
{
    /// <summary>
    /// How a processing run ended.
    /// </summary>
    public enum EProcessDoneState
    {
        Success = 0, Successful = Success, Done = Success, Completed = Success, Finished = Success, Normal = Success, PreviewDone = Success,
        Cancelled = 1, Aborted = Cancelled, Abord = Cancelled, Abrupt = Cancelled, Stopped = Cancelled,
        Error = 2, Failed = Error, TonemappingError = Error,
    }
}
