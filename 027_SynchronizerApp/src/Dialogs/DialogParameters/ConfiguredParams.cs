/*
 * Immutable pair of a CloudSpace and a sync root path, grouped into PreferencesDialogParameters as
 * the configured info.
 */
using SynchronizerApp.ViewModels;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class ConfiguredParams
    {
        public ConfiguredParams(CloudSpace cloudSpace, string syncRootPath)
        {
            CloudSpace = cloudSpace;
            SyncRootPath = syncRootPath;
        }

        public CloudSpace CloudSpace { get; }

        public string SyncRootPath { get; }
    }
}
