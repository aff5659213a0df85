/*
 * Starts an external service executable with the /runAsChild argument and finds running instances
 * by process name. The name is the executable name without its extension. RequestLaunch starts a
 * process only when none with that name exists, while Launch always starts one.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Core;

public class CollaborationServiceLauncher : IServiceLauncher
{
    private readonly string collaborationExeName;
    private readonly string collaborationProcessName;
    private readonly ILogger logger;

    public CollaborationServiceLauncher(
        ILogger logger,
        string collaborationExeName)
    {
        this.logger = logger;
        this.collaborationExeName = collaborationExeName;
        // Process lookups use the bare name, so "Collab.exe" is matched as "Collab".
        collaborationProcessName = Path.GetFileNameWithoutExtension(collaborationExeName);
    }

    public void RequestLaunch()
    {
        if (IsAlreadyRunning())
        {
            logger.LogInfo($"Skip starting {collaborationExeName} since it is already running.");
            return;
        }

        LaunchCore();
    }

    public void Launch()
    {
        LaunchCore();
    }

    public int GetRunningServiceProccessId()
    {
        var process = Process.GetProcessesByName(collaborationProcessName).FirstOrDefault();
        // Returns -1 when no process matches; when several match, the first one returned is used.
        return process?.Id ?? -1;
    }

    public void LaunchCore()
    {
        logger.LogInfo($"Starting service {collaborationExeName}");

        var processInfo = new ProcessStartInfo
        {
            FileName = collaborationExeName,
            UseShellExecute = false,
            Arguments = "/runAsChild"
        };

        // Disposing releases only this Process object's handle, and the started service keeps
        // running.
        using var process = new Process { StartInfo = processInfo };
        process.Start();
    }

    private bool IsAlreadyRunning()
    {
        return Process.GetProcessesByName(collaborationProcessName).Any();
    }
}
