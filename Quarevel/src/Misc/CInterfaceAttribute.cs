using System;

namespace Quarevel.Misc
{
    /// <summary>
    /// Marks a method of InteropPM that hands its call to the image engine.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CInterfaceAttribute : Attribute
    {
    }
}
