/*
 * Step keys for the drive-setup wizard; each value equals its own constant name.
 */
namespace SynchronizerApp.Login;

public static class SetupDriveWizardSteps
{
    public const string SetupSyncFolder = nameof(SetupSyncFolder);

    public const string Close = nameof(Close);

    public const string SwitchAccount = nameof(SwitchAccount);
}
