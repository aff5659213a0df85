/*
 * Answers whether products are installed: any product of a module, or TelreZo, the office suite or
 * PdfExtra for a given DeploymentType.
 */
using QuareFen.Platform;

namespace QuareFen.Windows.Installations;

public interface IAppInstallStateChecker
{
    bool IsAnyProductInstalled(Modules.Modules module);
    bool IsTelreZoInstalled(DeploymentType deploymentType);
    bool IsOfficeSuiteInstalled(DeploymentType deploymentType);
    bool IsPdfExtraInstalled(DeploymentType deploymentType);
}
