/*
 * Reports a COMException to telemetry with its HResult attached as uppercase hex; for example,
 * -2147024891 is stored as "80070005".
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using QuareFen.Telemetry;
using Windows.ApplicationModel;

namespace QuareFen.Packages
{
    static class TelemetryExtensions
    {
        public static void SendComException(this ITelemetry telemetry, COMException comException)
        {
            // The message and properties are passed as null, so only the HResult entry is stored.
            telemetry.SendException(
                exceptionMessage: null,
                exception: comException,
                propertiesDictionary: null,
                dictionaryWithElementNamesForStorage: new Dictionary<string, string>
                {
                    [nameof(COMException.HResult)] = $"{comException.HResult:X}"
                },
                false);
        }
    }
}
