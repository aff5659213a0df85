/*
 * Step identifiers for the migration wizard; each constant's value equals its own name, e.g.
 * Cleanup is "Cleanup".
 */
namespace MiraLor.Controls.Dialogs.MsiToMsixMigration
{
    internal class MsiToMsixMigrationWizardSteps
    {
        public const string WelcomeAnimation = nameof(WelcomeAnimation);
        public const string Welcome = nameof(Welcome);
        public const string Cleanup = nameof(Cleanup);
    }
}
