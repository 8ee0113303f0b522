using System;

namespace Velbebex.MVVM.IoC
{
    /// <summary>
    /// Marks the constructor that the container calls when a type has more than one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor)]
    public sealed class IoCConstructorAttribute : Attribute
    {
    }
}
