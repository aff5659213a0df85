/*
 * Defines logging severities as single-bit flags so that several can be combined in one uint
 * value, as the ILogger.LogTypes property does.
 */
using System;
using WinRT;

#pragma warning disable CS0108 // disable warnings for type hiding inherited member (keyword new is omitted)
#pragma warning disable CS0169 // disable warnings for unused event
#pragma warning disable CS0649 // disable warnings for unused fields
namespace EvviTo
{
    [global::WinRT.WindowsRuntimeType("EvviTo")]
    [global::WinRT.WinRTExposedType(typeof(global::WinRT.EnumTypeDetails<global::EvviTo.LogType>))]
    [Flags]
    public enum LogType : uint
    {
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 4,
        Debug = 8,
        Trace = 16,
        /// <summary>
        /// All ORs the five bits: 1 + 2 + 4 + 8 + 16 = 31, while None (0) selects no severity.
        /// </summary>
        All = Info | Warning | Error | Debug | Trace,
    }
}
#pragma warning restore CS0108
#pragma warning restore CS0169
#pragma warning restore CS0649
