/*
 * Adapts the registry helper's OfficeSuite installed check to IMsiInstallationChecker, creating a
 * new helper on each call.
 */
using MiraLor.Utils;

namespace MiraLor.Controls.Dialogs.MsiToMsixMigration
{
    internal class OfficeSuiteMsiInstallationChecker : IMsiInstallationChecker
    {
        public bool IsInstalled()
        {
            var checker = new QuarefenRegistries();
            return checker.IsOfficeSuiteInstalled();
        }
    }
}
