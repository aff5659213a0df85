/*
 * Stores the arguments this process should be restarted with in local app settings. The key is
 * built from the process name and id, so each running instance keeps its own entry. Register saves
 * a JSON record of the process name and arguments, using either generated restore arguments for
 * this process id or arguments the caller supplies. Unregister removes the entry.
 * GetRestartParameters returns the whole stored JSON string, not just the arguments, or an empty
 * string when the entry is absent or empty.
 */
using System.Diagnostics;
using System.Text.Json;
using QuareFen.Windows.CommandLine;
using QuareFen.Windows.Serialization;

namespace QuareFen.Windows.ApplicationRestart;

/// <summary>
/// Implements application register functions for RestartAppAfterUpdate scenario.
/// </summary>
public class LocalSettingsApplicationRestartRegister : IApplicationRestartRegister
{
    private readonly Process currentProcess;

    private readonly string appSettingsKey;

    private readonly ILocalAppSettings localAppSettings;

    public LocalSettingsApplicationRestartRegister(ILocalAppSettings localAppSettings)
    {
        this.currentProcess = Process.GetCurrentProcess();
        // For example, a process named app with id 4120 uses the key Restart_app_4120, and it only
        // sees the entry written under its own name and id.
        this.appSettingsKey = $"Restart_{this.currentProcess.ProcessName}_{this.currentProcess.Id}";
        this.localAppSettings = localAppSettings;
    }

    public void Register()
    {
        var info = new ApplicationRestartRegisterInfo(currentProcess.ProcessName, CommandLine.ArgumentsBuilder.GetApplicationRestoreArguments(currentProcess.Id));
        // Overwrites any earlier entry for this instance, serializing through the source-generated
        // JSON context.
        localAppSettings.Set(appSettingsKey, JsonSerializer.Serialize(info, WindowsJsonSourceGenerationContext.Default.ApplicationRestartRegisterInfo));
    }

    public void Register(string commandLineArguments)
    {
        var info = new ApplicationRestartRegisterInfo(currentProcess.ProcessName, commandLineArguments);
        localAppSettings.Set(appSettingsKey, JsonSerializer.Serialize(info, WindowsJsonSourceGenerationContext.Default.ApplicationRestartRegisterInfo));
    }

    public void Unregister()
    {
        localAppSettings.Remove(appSettingsKey);
    }

    public string GetRestartParameters()
    {
        string parameters = string.Empty;

        // Both a missing key and a stored null or empty string produce the empty default.
        if (localAppSettings.Contains(appSettingsKey))
        {
            string lastPlan = localAppSettings.Get<string>(appSettingsKey);

            if (!String.IsNullOrEmpty(lastPlan))
            {
                parameters = lastPlan;
            }
        }

        return parameters;
    }
}
