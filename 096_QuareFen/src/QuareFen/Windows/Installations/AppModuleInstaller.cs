/*
 * Acquires a module by deploying its App Installer package in-process, with the module mapped to a
 * package name and then, through the injected provider, to an App Installer file URI.
 */
namespace QuareFen.Windows.Installations;

using Modules = QuareFen.Modules.Modules;

public class AppModuleInstaller(IUpdateUriProvider updateUriProvider, IAppInstallStateChecker installStateChecker) : AppModuleInstallerBase(installStateChecker)
{
    public override bool InstallsInApp => true;

    public override async Task<AppAcquireResult> GetAsync(Modules module, IProgress<uint> progress)
    {
        bool installationResult = await AppInstallerDeploymentOperation.DeployAsync(updateUriProvider.GetUpdateUri(GetApplicationName(module)), progress, CancellationToken.None);
        // An unregistered package becomes OtherError, and exceptions from deployment propagate.
        return installationResult ? AppAcquireResult.Success : AppAcquireResult.OtherError;
    }
}
