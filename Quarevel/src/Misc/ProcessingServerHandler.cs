using Quarevel.Engine;

namespace Quarevel.Misc
{
    /// <summary>
    /// Hands each image operation of InteropPM, by its name and argument array, to the image
    /// engine and returns the engine's boxed result.
    /// </summary>
    public class ProcessingServerHandler
    {
        private static readonly ProcessingServerHandler instance = new ProcessingServerHandler();

        public static ProcessingServerHandler Instance { get { return instance; } }

        public object ServerCall(string operation, object[] args)
        {
            return ImageEngine.Call(operation, args);
        }
    }
}
