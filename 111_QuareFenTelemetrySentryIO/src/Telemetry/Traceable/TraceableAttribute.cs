using System;

namespace QuareFen.Telemetry.Traceable
{
    /// <summary>
    /// Marks a class whose work is traced by the telemetry.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TraceableAttribute : Attribute
    {
    }
}
