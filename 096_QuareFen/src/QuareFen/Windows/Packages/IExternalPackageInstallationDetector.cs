/*
 * Checks whether an external package id is installed and returns its version through the out
 * parameter.
 */
using System;

namespace QuareFen.Windows.Packages;

public interface IExternalPackageInstallationDetector
{
    bool IsPackageInstalled(string packageId, out Version installedVersion);
}
