/*
 * Rebuilds the app's background task registrations from scratch each time
 * RegisterTasksOnUpdateAsync runs. Every task in BackgroundTaskRegistration.AllTasks is
 * unregistered first, then background access is requested. Each BackgroundTaskDefinition is then
 * turned into a BackgroundTaskBuilder and registered in the order given. Denied access and
 * per-task registration failures are logged rather than thrown, so one bad definition does not
 * stop the others. All progress is reported through the injected logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;

using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;

namespace QuareFen.Windows.BackgroundTasks;

/// <summary>
/// Manages the registration of background tasks on application update.
/// This class provides a systematic way to unregister all existing tasks
/// and register a new set of tasks defined by the calling application.
/// </summary>
public class BackgroundTaskRegistrationManager
{
    private readonly ILogger logger;
    private readonly ITelemetry telemetry;

    public BackgroundTaskRegistrationManager(ILogger logger, ITelemetry telemetry)
    {
        this.logger = logger;
        this.telemetry = telemetry;
    }


    /// <summary>
    /// The main method to be called from the application's startup code (e.g., App.xaml.cs).
    /// Unregisters all existing background tasks and re-registers all defined
    /// background tasks to ensure they are up-to-date with the current app version.
    /// </summary>
    /// <param name="taskDefinitions">A collection of tasks to be registered. Their order matters.</param>
    public async Task RegisterTasksOnUpdateAsync(IEnumerable<BackgroundTaskDefinition> taskDefinitions)
    {
        logger.LogInfo("--- Starting background task registration check (version-based) ---");

        // Unregistering comes before the access request, so old tasks are removed even when access
        // turns out to be denied.
        UnregisterAllTasks();

        BackgroundAccessStatus accessStatus = await BackgroundExecutionManager.RequestAccessAsync();
        logger.LogInfo($"Background access status: {accessStatus}");
        // Denial only produces a warning; registration is still attempted for every definition.
        if (accessStatus == BackgroundAccessStatus.DeniedByUser ||
            accessStatus == BackgroundAccessStatus.DeniedBySystemPolicy)
        {
            logger.LogWarn($"Background access status is '{accessStatus}', but proceeding with registration.");
        }


        // With no definitions the app is left with no registered tasks, since all were already
        // unregistered. Any() enumerates the sequence here and RegisterAllTasks enumerates it
        // again, so a lazily built sequence is evaluated twice.
        if (!taskDefinitions.Any())
        {
            logger.LogWarn("No task definitions provided. Skipping registration process.");
        }
        else
        {
            RegisterAllTasks(taskDefinitions);
        }

        logger.LogInfo("--- Background task registration process finished ---");
    }

    private void RegisterAllTasks(IEnumerable<BackgroundTaskDefinition> taskDefinitions)
    {
        foreach (var definition in taskDefinitions)
        {
            // A definition needs a name, an entry point and a trigger; lacking any one, it is
            // skipped with a warning. Conditions and IsNetworkRequested are optional.
            if (string.IsNullOrWhiteSpace(definition.TaskName) ||
                string.IsNullOrWhiteSpace(definition.TaskEntryPoint) ||
                definition.Trigger == null)
            {
                logger.LogWarn("Skipping an invalid or incomplete task definition.");
                continue;
            }

            logger.LogInfo($"Configuring task: '{definition.TaskName}' with trigger '{definition.Trigger.GetType().Name}'.");

            var builder = new BackgroundTaskBuilder
            {
                Name = definition.TaskName,
                TaskEntryPoint = definition.TaskEntryPoint,
                IsNetworkRequested = definition.IsNetworkRequested
            };

            builder.SetTrigger(definition.Trigger);

            if (definition.Conditions != null && definition.Conditions.Any())
            {
                foreach (var condition in definition.Conditions)
                {
                    builder.AddCondition(condition);
                    logger.LogInfo($"  - Added condition: {condition.GetType().Name}");
                }
            }

            // Only Register is inside the try, so a registration failure is logged and the loop
            // moves on to the next definition.
            try
            {
                builder.Register();
                logger.LogInfo($"Successfully registered '{definition.TaskName}'.");
            }
            catch (Exception ex)
            {
                logger.LogError($"Failed to register '{definition.TaskName}'. Error: {ex.Message}", ex);
                logger.LogWarn("HINT: This often means the TaskEntryPoint in code does not exactly match the EntryPoint in the Package.appxmanifest file.");
            }
        }
    }

    private void UnregisterAllTasks()
    {
        logger.LogInfo("Unregistering all existing background tasks for a clean slate...");
        var allTasks = BackgroundTaskRegistration.AllTasks;
        // The early return only changes the log message; the loop below would do nothing on an
        // empty map.
        if (!allTasks.Any())
        {
            logger.LogInfo("No tasks were found to unregister.");
            return;
        }

        foreach (var taskPair in allTasks)
        {
            // Passing true also cancels any running instance of the task, not just its future
            // triggers.
            taskPair.Value.Unregister(true);
        }
        logger.LogInfo("All old tasks have been unregistered.");
    }

    private string GetAppVersion()
    {
        var version = MSPackage.Current.Id.Version;
        return $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
    }
}
