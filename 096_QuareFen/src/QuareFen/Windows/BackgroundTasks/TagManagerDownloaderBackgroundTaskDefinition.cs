/*
 * Defines the tag manager download task, registered like any other BackgroundTaskDefinition,
 * requesting network access and gated on internet availability.
 */
using Windows.ApplicationModel.Background;

using QuareFen.Constants;

namespace QuareFen.Windows.BackgroundTasks;

public class TagManagerDownloaderBackgroundTaskDefinition : BackgroundTaskDefinition
{
    public TagManagerDownloaderBackgroundTaskDefinition()
    {
        TaskName = "TagManagerDownloaderBackgroundTask_TimeTrigger";
        TaskEntryPoint = "BrameDor.TagManagerDownloader.BackgroundTask.TagManagerDownloaderBackgroundTask";
        // 24 * 60 = 1440 minutes, so it fires once a day; false keeps it recurring.
        Trigger = new TimeTrigger(24 * 60, false);
        IsNetworkRequested = true;
        Conditions = [
            new SystemCondition(SystemConditionType.InternetAvailable)
        ];
    }
}
