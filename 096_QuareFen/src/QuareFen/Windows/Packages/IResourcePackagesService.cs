/*
 * Manages resource packages: it maps a language id to a resource id, checks and installs a
 * resource package with a progress callback, registers already installed ones, and raises
 * CloseAppRequestedBySystem. Installing is asynchronous and reports success as a bool; registering
 * is synchronous, also returns a bool and also takes a token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows.Packages;

public interface IResourcePackagesService
{
    Task<bool> InstallResourcePackage(string resourceId, Action<string, uint> progressCallback, CancellationToken cancellationToken);
    bool RegisterInstalledResourcePackages(IEnumerable<string> resourceIds, CancellationToken cancellationToken);
    bool IsInstalled(string resourceId);
    string GetResourceId(string languageId);
    event EventHandler CloseAppRequestedBySystem;
}
