/*
 * Persists update bookkeeping as three independent records: staged update info, the last known app
 * version and the date of the first uninstall attempt. Staged info and the first-attempt date can
 * each be written, read through a Try method and cleared; the last known version can only be
 * written and read.
 */
using System;

namespace QuareFen.Windows.Packages;

public interface IPackageUpdateRepository
{
    void ClearStagedUpdateInfo();
    void ClearFirstUninstallAttemptDate();
    void WriteStagedUpdateInfo(PackageUpdateInfo packageUpdateInfo);
    bool TryReadStagedUpdateInfo(out PackageUpdateInfo packageUpdateInfo);
    void WriteLastKnownVersion(Version version);
    bool TryReadLastKnownVersion(out Version currentVersion);
    void WriteFirstUninstallAttemptDate(DateTimeOffset firstUninstallAttemptDate);
    bool TryReadFirstUninstallAttemptDate(out DateTimeOffset firstUninstallAttemptDate);
}
