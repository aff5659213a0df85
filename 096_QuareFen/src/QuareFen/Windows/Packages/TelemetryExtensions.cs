using System.Collections.Generic;
using System.Runtime.InteropServices;
using QuareFen.Telemetry;

namespace QuareFen.Windows.Packages;

/// <summary>
/// Telemetry helpers for package deployment errors.
/// </summary>
public static class TelemetryExtensions
{

    /// <summary>
    /// Should use this only when debugging or when investigating specific problems. Otherwise it might flood the telemetry with irrelevant errors.
    /// </summary>
    /// <example>
    /// catch (System.Runtime.InteropServices.COMException comException)
    /// {
    ///     logger.LogError(comException);
    /// 
    ///     telemetry.SendComException(comException);
    /// }
    /// </example>
    /// <param name="comException">The exception that you can catch from an operation that failed. </param>
    public static void SendComException(this QuareFen.Telemetry.ITelemetry telemetry, COMException comException, bool sendMultiple = false)
    {
        // The HResult is sent as uppercase hex, for example -2147024891 becomes "80070005", so it
        // can be matched against Windows error codes.
        telemetry.SendException(exception: comException, errorInfo: new Dictionary<string, string>
        {
            { "HResult", comException.HResult.ToString("X") }
        }, sendMultiple: sendMultiple);
    }
}
