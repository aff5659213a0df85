/*
 * Shared base for module installers. Install state is delegated to the injected checker, and
 * package IDs come from a fixed module-to-package-name mapping that derived classes also use when
 * acquiring a module.
 */
namespace QuareFen.Windows.Installations;

using Modules = QuareFen.Modules.Modules;

public abstract class AppModuleInstallerBase(IAppInstallStateChecker installStateChecker) : IAppModuleInstaller
{
    public abstract bool InstallsInApp { get; }

    public abstract Task<AppAcquireResult> GetAsync(Modules module, IProgress<uint> progress);

    public bool IsInstalled(Modules module)
    {
        return installStateChecker.IsAnyProductInstalled(module);
    }

    /// <summary>
    /// The package ID and the application name are the same string, so the two always stay in step.
    /// </summary>
    public string GetPackageId(Modules module) => GetApplicationName(module);

    /// <summary>
    /// Any module not listed here maps to the drarator package name.
    /// </summary>
    protected static string GetApplicationName(Modules module) => module switch
    {
        Modules.PdfExtra => "com.quarefen.windows.appx.galletra",
        Modules.Drive => "com.quarefen.windows.appx.telrezo",
        _ => "com.quarefen.windows.appx.drarator",
    };
}
