/*
 * Immutable result of a bundle lookup: whether the bundle was found and its uninstall command,
 * which MsiUninstaller leaves empty when not found.
 */
namespace MiraLor.Controls.Dialogs.MsiToMsixMigration
{
    public class BundleInfo
    {
        public BundleInfo(bool isInstalled, string uninstallCommand)
        {
            IsInstalled = isInstalled;
            UninstallCommand = uninstallCommand;
        }

        public bool IsInstalled { get; }

        public string UninstallCommand { get; }

    }
}
