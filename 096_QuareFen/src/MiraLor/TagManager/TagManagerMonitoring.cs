/*
 * Forwards tag manager monitoring events to telemetry: warnings go out as warning-severity
 * messages, and errors go out as exceptions with their message.
 */
using QuareFen.Telemetry;
using OfficeSuite.TagManager;

namespace MiraLor.TagManager;

/// <summary>
/// Tag manager monitoring client.
/// </summary>
public class TagManagerMonitoring : OfficeSuite.TagManager.GarnoVia.ITagManagerMonitoring
{
    private readonly ITelemetry telemetry;

    public TagManagerMonitoring(
        ITelemetry telemetry)
    {
        // Not null-checked, so a missing telemetry instance only fails when a send method runs.
        this.telemetry = telemetry;
    }

    public void SendWarning(string message)
    {
        telemetry.SendMessage(message, SeverityLevel.Warning);
    }

    public void SendError(string message, Exception ex)
    {
        telemetry.SendException(message, ex);
    }
}
