/*
 * Shared constants: the sync folder name, the same literal AutomationSetup appends, and terms
 * address.
 */
namespace SynchronizerApp.Configurations;

public static class AppConstants
{
    public const string SyncFolder = "TelreZo";

    public const string TermsOfUseUrl = "https://cloud-drive.example/terms-of-use";
}
