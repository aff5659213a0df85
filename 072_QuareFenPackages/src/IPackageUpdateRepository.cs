using System;

namespace QuareFen.Packages;

/// <summary>
/// Stores update state for the current user, keeping the staging date, the first uninstall attempt
/// and the last known version.
/// </summary>
public interface IPackageUpdateRepository
{
    /// <summary>
    /// Clear staged package date.
    /// </summary>
    public void ClearStagedPackageDate();

    /// <summary>
    /// Clear last uninstall attempt date.
    /// </summary>
    public void ClearFirstUninstallAttemptDate();

    /// <summary>
    /// Writes the date and time when the package update was staged.
    /// <para>If the operation fails, nothing happens.</para>
    /// </summary>
    public void WriteLastStagedVersionDate(DateTimeOffset stagedDateTime);
 
    /// <summary>
    /// Reads the date and time when the package update was staged.
    /// <para>The function returns true if the operation was successful; otherwise, false.</para>
    /// </summary>
    public bool TryReadLastStagedVersionDate(out DateTimeOffset stagedDateTime);
    
    /// <summary>
    /// Writes out the last known version of the package.
    /// <para>If the operation fails, nothing happens.</para>
    /// </summary>
    public void WriteLastKnownVersion(Version version);

    /// <summary>
    /// Reads the last known version of the package.
    /// <para>The function returns true if the operation was successful; otherwise, false.</para>
    /// </summary>
    public bool TryReadLastKnownVersion(out Version currentVersion);

    /// <summary>
    /// Writes the date and time when the first uninstall attempt was made.
    /// <para>If the operation fails, nothing happens.</para>
    /// </summary>
    public void WriteFirstUninstallAttemptDate(DateTimeOffset firstUninstallAttemptDate);

    /// <summary>
    /// Reads the date and time when the first uninstall attempt was made.
    /// <para>The function returns true if the operation was successful; otherwise, false.</para>
    /// </summary>
    public bool TryReadFirstUninstallAttemptDate(out DateTimeOffset firstUninstallAttemptDate);
}
