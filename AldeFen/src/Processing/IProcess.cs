/*
 * A process is started with a callback that receives the process and its end state, and can be
 * stopped.
 */
namespace AldeFen.Processing
{
    public delegate void ProcessingDoneHandler(IProcess process, Quarevel.Misc.EProcessDoneState state);
    
    public interface IProcess
    {
        void StartProcess(ProcessingDoneHandler callBack);
        void StopProcessing();
        ProgressNotifier ProgressMeter { get; set; }
    }
}
