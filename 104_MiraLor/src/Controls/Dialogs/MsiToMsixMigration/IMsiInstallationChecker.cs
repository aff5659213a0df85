/*
 * Answers through IsInstalled, as a boolean, whether an MSI installation is detected.
 */
using QuareFen.Configuration.Installer;

namespace MiraLor.Controls.Dialogs.MsiToMsixMigration
{
    public interface IMsiInstallationChecker
    {
        bool IsInstalled();
    }
}
