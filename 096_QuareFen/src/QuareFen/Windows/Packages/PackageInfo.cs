using System;

namespace QuareFen.Windows.Packages;

/// <summary>
/// Represents a returned information of a package.
/// </summary>
/// <param name="FamilyName">Gets the family name of the package.</param>
/// <param name="MsixBundleUri">Gets the URI of the package.</param>
public record PackageInfo(string FamilyName, Uri MsixBundleUri);
