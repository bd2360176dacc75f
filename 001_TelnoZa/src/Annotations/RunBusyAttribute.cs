using System;

namespace TelnoZa.Annotations
{
    /// <summary>
    /// Marks a command handler that runs while the view model is busy.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class RunBusyAttribute : Attribute
    {
    }
}
