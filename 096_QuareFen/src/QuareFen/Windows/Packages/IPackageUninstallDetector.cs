/*
 * Polls at pollInterval, for up to maxWait, for the removal of a package by full name, and returns
 * whether the removal was detected.
 */
using System;

namespace QuareFen.Windows.Packages;

public interface IPackageUninstallDetector
{
    bool TryDetectRemoveOf(string packageFullName, TimeSpan maxWait, TimeSpan pollInterval);
}
