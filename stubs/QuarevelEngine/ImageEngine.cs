// Stand-in for the native image libraries and their processing server: ProcessingServerHandler
// hands every InteropPM operation here by name. Only the operations a job reaches are written,
// each computing a plain result from its input.
using System;
using System.Collections.Generic;

namespace Quarevel.Engine
{
    public static partial class ImageEngine
    {
        private delegate object Operation(object[] args);

        private static readonly Dictionary<string, Operation> operations = new Dictionary<string, Operation>();

        private static void Register(string name, Operation operation)
        {
            operations[name] = operation;
        }

        public static object Call(string name, object[] args)
        {
            Operation operation;
            lock (operations)
            {
                if (operations.Count == 0)
                    RegisterAll();
                operations.TryGetValue(name, out operation);
            }
            if (operation == null)
                throw new NotSupportedException("The image engine stand-in has no operation '" + name + "'.");
            return operation(args);
        }

        static partial void RegisterAll();
    }
}
