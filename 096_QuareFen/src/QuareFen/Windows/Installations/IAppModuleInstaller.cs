/*
 * Checks, identifies and acquires app modules: each module maps to a package id, GetAsync reports
 * uint progress and returns an AppAcquireResult, and InstallsInApp tells whether installing
 * happens inside the app.
 */
using System;
using System.Threading.Tasks;

namespace QuareFen.Windows.Installations;

public interface IAppModuleInstaller
{
    bool IsInstalled(Modules.Modules module);
    string GetPackageId(Modules.Modules module);
    Task<AppAcquireResult> GetAsync(Modules.Modules module, IProgress<uint> progress);
    bool InstallsInApp { get; }
}
