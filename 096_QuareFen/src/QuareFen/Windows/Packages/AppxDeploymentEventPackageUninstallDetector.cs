using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.Threading;

namespace QuareFen.Windows.Packages;

/// <summary>
/// Detects a per-user removal of a specific package by reading the Windows AppX
/// Deployment Server "Operational" event log (<c>Microsoft-Windows-AppXDeploymentServer/Operational</c>).
/// Event id <b>603</b> ("Package X is being removed for the current user.") carries
/// OperationId = 2 (Remove) and the affected package's full name as its second property.
/// We poll the log until we observe such an event whose timestamp is no older than
/// <c>maxWait</c> before the call, or until <c>maxWait</c> has elapsed.
/// </summary>
public sealed class AppxDeploymentEventPackageUninstallDetector : IPackageUninstallDetector
{
    private const string DeploymentLogName = "Microsoft-Windows-AppXDeploymentServer/Operational";
    private const string DeploymentProviderName = "Microsoft-Windows-AppXDeployment-Server";
    private const int RemoveStartedEventId = 603;
    private const int RemoveOperation = 2; // 0=Install, 1=Register, 2=Remove

    // AppXDeploymentServer/Operational event 603 has exactly two properties:
    //   [0] DeploymentOperation (UInt16)  — 0=Install, 1=Register, 2=Remove
    //   [1] ResultantPackageFullName      — the affected package's full name
    private const int IndexDeploymentOperation = 0;
    private const int IndexPath = 1;

    private readonly ILogger logger;

    public AppxDeploymentEventPackageUninstallDetector(ILogger logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Returns false straight away for a null or empty name. Otherwise it blocks the calling
    /// thread, rescanning the whole log every pollInterval until a match is found or maxWait has
    /// passed.
    /// </summary>
    public bool TryDetectRemoveOf(string packageFullName, TimeSpan maxWait, TimeSpan pollInterval)
    {
        if (string.IsNullOrEmpty(packageFullName))
        {
            return false;
        }

        // The look-back window and the deadline both sit maxWait away from the same start. With
        // maxWait of 30s, events from 30s before the call count, and polling stops 30s after it.
        var endTimeUtc = DateTime.Now;
        var cutoff = endTimeUtc - maxWait;
        var deadline = endTimeUtc + maxWait;

        while (true)
        {
            if (TryFindMatch(packageFullName, cutoff))
            {
                return true;
            }
            if (DateTime.Now >= deadline)
            {
                return false;
            }
            Thread.Sleep(pollInterval);
        }
    }

    /// <summary>
    /// Scans every 603 event from this provider in the log, not just new ones, and returns true on
    /// the first Remove event for the package at or after the cutoff. Any query failure is logged
    /// and counts as no match.
    /// </summary>
    private bool TryFindMatch(string packageFullName, DateTime cutoff)
    {
        string xpath;
        EventRecord evt;

        try
        {
            // XPath restricts the result set to Provider=<name> and EventID=603 server-side;
            // operation-and-package filtering happens in-process below.
            xpath = string.Format(
                CultureInfo.InvariantCulture,
                "*[System[Provider[@Name='{0}'] and (EventID={1})]]",
                DeploymentProviderName,
                RemoveStartedEventId);

            var query = new EventLogQuery(DeploymentLogName, PathType.LogName, xpath);

            using (var reader = new EventLogReader(query))
            {
                while ((evt = reader.ReadEvent()) != null)
                {
                    using (evt)
                    {
                        // Skip events older than the cutoff
                        if ((evt.TimeCreated ?? DateTime.MinValue) < cutoff)
                        {
                            continue;
                        }

                        // The package name is read at index 1, so events with fewer than two
                        // properties cannot be matched.
                        if (evt.Properties == null || evt.Properties.Count <= IndexPath)
                        {
                            continue;
                        }

                        int operation;
                        try
                        {
                            // A property value that does not convert to an integer skips only that
                            // event, not the rest of the scan.
                            operation = Convert.ToInt32(evt.Properties[IndexDeploymentOperation].Value,
                                CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            continue;
                        }

                        if (operation != RemoveOperation)
                        {
                            continue;
                        }

                        var matchesPackage = string.Equals(
                            evt.Properties[IndexPath].Value?.ToString() ?? string.Empty,
                            packageFullName,
                            StringComparison.OrdinalIgnoreCase);
                        if (matchesPackage)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogWarn("AppxDeploymentEventPackageUninstallDetector: event-log scan failed.", ex);
        }

        return false;
    }
}
