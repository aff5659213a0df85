/*
 * Defines the disaster recovery background task: a recurring time-triggered task that requests
 * network access and runs only while the internet is available.
 */
using Windows.ApplicationModel.Background;

using QuareFen.Constants;

namespace QuareFen.Windows.BackgroundTasks;

public class DisasterRecoveryBackgroundTaskDefinition : BackgroundTaskDefinition
{
    public DisasterRecoveryBackgroundTaskDefinition(IEnvironmentContext environmentContext)
    {
        TaskName = "DisasterRecoveryBackgroundTaskDefinition_TimeTrigger";
        TaskEntryPoint = "QuareFenDisasterRecovery.BackgroundTask";

        // Any non-production environment fires every 15 minutes, and production every 240 minutes
        // (four hours). The false argument makes the trigger recurring rather than one-shot.
        if (environmentContext.GetEnvironment() != EnvironmentType.Production)
        {
            Trigger = new TimeTrigger(15, false);
        }
        else
        {
            Trigger = new TimeTrigger(240, false);
        }

        IsNetworkRequested = true;
        Conditions = [
            new SystemCondition(SystemConditionType.InternetAvailable)
        ];
    }
}
