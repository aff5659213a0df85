/*
 * Extension methods that let a telemetry scope attach the current process's log files, or another
 * process's, through MSLog.
 */
using QuareFen.Telemetry;

namespace MiraLor.Utils.Logger;

public static class LogHelpers
{
    public static void AttachLogs(this IScope scope)
    {
        MSLog.AttachLogsToTelemetryScope(scope);
    }

    public static void AttachProcessLogs(this IScope scope, int processId)
    {
        MSLog.AttachLogsToTelemetryScope(scope, processId);
    }
}
