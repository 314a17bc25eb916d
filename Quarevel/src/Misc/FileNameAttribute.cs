using System;

namespace Quarevel.Misc
{
    /// <summary>
    /// Marks an InteropPM argument that carries a file path.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class FileNameAttribute : Attribute
    {
    }
}
