/*
 * Passes each sendEvent message and data dictionary straight to MsTelemetry.SendEvent, with null
 * as the third argument.
 */
using QuareFen.Telemetry;
using System.Collections.Generic;
using MSTelemetry = QuareFen.Telemetry;

namespace Spreadsheet.Utils
{
    public class ExcelLibCrashlytics : ExcelLibInterop.ICrashlytics
    {
        public override void sendEvent(string message, Dictionary<string, object> data)
        {
            QuareFen.Telemetry.MsTelemetry.SendEvent(message, data, null);
        }
    }
}
