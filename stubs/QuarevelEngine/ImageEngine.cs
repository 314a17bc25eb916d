// Stand-in for the native image libraries and their processing server: ProcessingServerHandler
// hands every InteropPM operation here by name. Each operation is a public static method
// `object name(object[] args)` of a class in this namespace, named as InteropPM names the
// operation; only the operations a job reaches are written, each computing a plain result from
// its input.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Quarevel.Engine
{
    public static class ImageEngine
    {
        private static Dictionary<string, MethodInfo> operations;

        public static object Call(string name, object[] args)
        {
            MethodInfo operation;
            lock (typeof(ImageEngine))
            {
                if (operations == null)
                    operations = FindOperations();
                operations.TryGetValue(name, out operation);
            }
            if (operation == null)
                throw new NotSupportedException("The image engine stand-in has no operation '" + name + "'.");
            try
            {
                return operation.Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        private static Dictionary<string, MethodInfo> FindOperations()
        {
            var found = new Dictionary<string, MethodInfo>();
            foreach (Type type in typeof(ImageEngine).Assembly.GetTypes())
            {
                if (type.Namespace != typeof(ImageEngine).Namespace || type == typeof(ImageEngine))
                    continue;
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    if (method.ReturnType == typeof(object) && parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]))
                        found[method.Name] = method;
                }
            }
            return found;
        }
    }
}
