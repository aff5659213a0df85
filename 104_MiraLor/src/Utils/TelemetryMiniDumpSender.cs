using System.Diagnostics;
using QuareFen.Diagnostics;
using QuareFen.Telemetry;

namespace MiraLor.Utils;

/// <summary>
/// Provides a controlled, sampling-based mechanism to capture and upload a minidump
/// for crashes associated with a specific process during error handling.
/// </summary>
/// <remarks>Use this class to automatically collect minidumps for selected errors in production environments,
/// aiding in diagnostics while controlling telemetry volume and server load.</remarks>
public class TelemetryMiniDumpSender
{
    private static readonly Random Random = new();

    /// <summary>
    /// Sends on roughly sampleRate of calls, e.g. 0.1 sends about one in ten; returns whether a
    /// send was attempted, not whether it succeeded.
    /// </summary>
    public static bool TrySend(Process process, string message, SeverityLevel severityLevel, double sampleRate = 0.1)
    {
        // Rejects values outside 0 to 1 (both ends allowed); 0 never sends and 1 always sends,
        // since NextDouble is below 1.
        if (sampleRate is < 0 or > 1)
            throw new ArgumentException("sampleRate must be between 0 and 1");

        bool shouldSend = false;
        if(Random.NextDouble() < sampleRate)
        {
            shouldSend = true;
            Send(process, message, severityLevel);
        }

        return shouldSend;
    }

    private static void Send(Process process, string message, SeverityLevel severityLevel)
    {
        //generate a temporary file path for the minidump
        string filePath = Path.Combine(Path.GetTempPath(), $"telemetry_mini_dump_{Guid.NewGuid()}.dmp");

        try
        {
            bool hasMiniDump = MiniDump.CaptureMiniDump(process, filePath);

            if (hasMiniDump)
            {
                // The scope is disposed at the end of this block, so the dump is attached only to
                // the message sent inside it.
                using var scope = MsTelemetry.Instance.WithScope(scope =>
                {
                    scope.AddMiniDump(filePath);
                });

                MsTelemetry.Instance.SendMessage($"{message} (with mini dump)", severityLevel);
            }
        }
        catch (Exception e)
        {
            MsTelemetry.Instance.SendEvent("mini dump failed to capture", null, new Dictionary<string, string>
            {
                {"message", message},
                {"Reason", e.ToString()}
            }, severityLevel);
        }
        finally
        {
            try
            {
                // Runs whether capture succeeded or failed, so partial dumps do not pile up in the
                // temp folder.
                if (File.Exists(filePath))
                    File.Delete(filePath);
            }
            catch
            {
            }
        }
    }
}
