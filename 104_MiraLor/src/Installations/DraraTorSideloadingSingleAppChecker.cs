/*
 * Reports a single-app install only when the installer registry lists exactly one optional module;
 * zero or several modules both give false.
 */
using QuareFen.Configuration.Installer;
using System.Linq;

namespace MiraLor.Installations
{
    public class DraraTorSideloadingSingleAppChecker : ISingleAppChecker
    {
        private readonly IInstallDataRegistries installDataRegistries;

        public DraraTorSideloadingSingleAppChecker(IInstallDataRegistries installDataRegistries)
        {
            this.installDataRegistries = installDataRegistries;
        }

        public bool IsSingleApp()
        {
            return installDataRegistries.ReadOptionalModules().Count() == 1;
        }
    }
}
