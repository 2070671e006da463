using System;

namespace BelmeZa
{
    /// <summary>
    /// Marks a behaviour that the launcher creates at boot, before it raises OnLaunched.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class FrimaManagerAttribute : Attribute
    {
    }
}
