/*
 * Asynchronously supplies the app's installer URL and MSIX package URL.
 */
namespace QuareFen.Windows;

public interface IAppUriProvider
{
    Task<string> GetAppInstallerUrlAsync(CancellationToken cancellationToken);
    Task<string> GetMsixUrlAsync(CancellationToken cancellationToken);
}
