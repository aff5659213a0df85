namespace QuareFen.Windows.Packages;

/// <summary>
/// Detects whether the package with the given full name is currently being updated
/// (i.e. another version of the same package is staged in the Windows package store).
/// </summary>
public interface IPackageUpdateDetector
{
    /// <summary>
    /// True when another version of the package is staged.
    /// </summary>
    bool IsBeingUpdated(string packageFullName);
}
