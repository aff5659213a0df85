/*
 * No-op IResourcePackagesService: it reports no resource ids and nothing installed, installs and
 * registrations return false, and it never raises CloseAppRequestedBySystem.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows.Packages;

public class NullResourcePackagesService : IResourcePackagesService
{
    public event EventHandler? CloseAppRequestedBySystem;

    public string GetResourceId(string languageId)
    {
        return string.Empty;
    }

    public Task<bool> InstallResourcePackage(string resourceId, Action<string, uint> progressCallback, CancellationToken cancellationToken)
    {
        // Completes immediately without calling the progress callback.
        return Task.FromResult(false);
    }

    public bool IsInstalled(string resourceId)
    {
        return false;
    }

    public bool RegisterInstalledResourcePackages(IEnumerable<string> resourceIds, CancellationToken cancellationToken)
    {
        return false;
    }
}
