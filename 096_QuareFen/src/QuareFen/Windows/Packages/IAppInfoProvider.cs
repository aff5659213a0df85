/*
 * Reports the current app's package data: whether a package exists, its name, publisher, version,
 * family and display names, the installed optional and resource packages, ApplicationName and
 * MsixFilePrefix. GetDeprecatedOptionalPackages takes all supported optional package names and
 * returns installed optional packages judged against that list.
 */
using System;
using System.Collections.Generic;

namespace QuareFen.Windows.Packages;

public interface IAppInfoProvider
{
    bool HasPackage { get; }

    string GetName();

    string GetPublisher();

    Version GetAppVersion();
    string GetAppFamilyName();
    string GetAppDisplayName();

    IEnumerable<InstalledOptionalPackage> GetOptionalPackages();

    IEnumerable<InstalledOptionalPackage> GetDeprecatedOptionalPackages(IEnumerable<string> allSupportedOptionalPackageNames);

    IEnumerable<InstalledResourcePackage> GetResourcePackages();

    string ApplicationName { get; }

    string MsixFilePrefix { get; }
}
