/*
 * Setup wizard step identifiers as string constants, each value equal to its own constant name.
 */
namespace SynchronizerApp.Windows.Login
{
    public static class SetupDriveWizardSteps
    {
        public const string SetupSyncFolder = "SetupSyncFolder";
        public const string Close = "Close";
        public const string SwitchAccount = "SwitchAccount";
    }
}
