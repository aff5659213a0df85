/*
 * Declares the Windows Runtime logging contract: one message method for each of five severities,
 * plus a LogTypes flag set that callers can read and replace on any implementation.
 */
using System;
using System.Runtime.InteropServices;
using WinRT;

#pragma warning disable CS0108 // disable warnings for type hiding inherited member (keyword new is omitted)
#pragma warning disable CS0169 // disable warnings for unused event
#pragma warning disable CS0649 // disable warnings for unused fields
namespace EvviTo
{
    /// <summary>
    /// The Guid is the interface identity across the Windows Runtime boundary, and the helper type
    /// names the ABI class that marshals its calls.
    /// </summary>
    [global::WinRT.WindowsRuntimeHelperType(typeof(global::ABI.EvviTo.ILogger))]
    [Guid("87B86218-C578-54E9-9B44-B6F6715675D9")]
    [global::WinRT.WindowsRuntimeType("EvviTo")]
    public interface ILogger
    {
        void LogInfo(string message);
        void LogWarning(string message);
        void LogError(string message);
        void LogDebug(string message);
        void LogTrace(string message);
        /// <summary>
        /// Holds a LogType flag combination, so Warning | Error stores 6 and All stores 31.
        /// </summary>
        global::EvviTo.LogType LogTypes { get; set; }
    }
}
#pragma warning restore CS0108
#pragma warning restore CS0169
#pragma warning restore CS0649
