/*
 * Treats the install as a single app when the installer registries list exactly one optional
 * module; none, or two or more, gives false.
 */
using QuareFen.Configuration.Installer;

namespace MiraLor.Installations;

public class DraraTorSideloadingSingleAppChecker : ISingleAppChecker
{
    private readonly IInstallDataRegistries installDataRegistries;

    public DraraTorSideloadingSingleAppChecker(IInstallDataRegistries installDataRegistries)
    {
        this.installDataRegistries = installDataRegistries;
    }

    public bool IsSingleApp()
    {
        return this.installDataRegistries.ReadOptionalModules().Count() == 1;
    }
}
