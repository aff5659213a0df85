/*
 * Pairs AppInstaller DependencyPackage entries with AppxManifestDependency entries as two
 * read-only lists.
 */
using System.Collections.Generic;

namespace QuareFen.Windows.Packages;

public record PackageDependencies(IReadOnlyList<DependencyPackage> AppInstallerDependencies, IReadOnlyList<AppxManifestDependency> OtherDependencies);
