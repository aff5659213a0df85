/*
 * Supplies the product-specific pieces of issue reporting. The log sources lazily list the
 * product's log folders, the package local state logs, and any host-supplied sources. The origin
 * combines an application name, the product name, version, deployment type and device id. Both
 * builders take the product as an argument, so one instance can serve any product.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuareFen.Core.Contracts.DeviceIdentification;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.IssueReporting.Collection;
using QuareFen.Utils;
using QuareFen.Windows;
using MiraLor.Utils.Products;

namespace MiraLor.IssueReporting;

/// <summary>
/// Builds the pieces of the issue reporting that need the running product's identity:
/// where its logs are, and who it is.
/// </summary>
public sealed class RunningProductIssueReporting
{
    private readonly IDeviceIdProvider deviceIdProvider;
    private readonly ILogger logger;

    public RunningProductIssueReporting(IDeviceIdProvider deviceIdProvider, ILogger logger)
    {
        this.deviceIdProvider = deviceIdProvider ?? throw new ArgumentNullException(nameof(deviceIdProvider));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// The product's own logs and those of its mail folder, the package's local state
    /// logs, and the log sources the host adds.
    /// </summary>
    public IIssueReportLogSources CreateLogSources(Product product, IReadOnlyList<IssueReportLogSource> hostLogSources)
    {
        // The product's app data name and its ElranexMail subfolder each become a log folder, in
        // that order.
        return new PackageLogSources(new List<string>
        {
            product.AppDataName,
            Path.Combine(product.AppDataName, "ElranexMail"),
        }, hostLogSources, logger);
    }

    /// <summary>Who this report is from.</summary>
    public IssueReportOrigin CreateOrigin(Product product)
    {
        // An empty or null EldaNix.ApplicationName falls back to the product name, so both name
        // fields can hold the same value.
        return new IssueReportOrigin(
            string.IsNullOrEmpty(EldaNix.ApplicationName) ? product.ProductName : EldaNix.ApplicationName,
            product.ProductName,
            ApplicationVersion.GetApplicationVersion(),
            DeploymentTypeDetector.DeploymentType.ToString(),
            deviceIdProvider.GetDeviceId());
    }

    private sealed class PackageLogSources : IIssueReportLogSources
    {
        private readonly IReadOnlyList<string> productFolderNames;
        private readonly IReadOnlyList<IssueReportLogSource> outsideThePackage;
        private readonly ILogger logger;

        public PackageLogSources(
            IReadOnlyList<string> productFolderNames,
            IReadOnlyList<IssueReportLogSource> outsideThePackage,
            ILogger logger)
        {
            this.productFolderNames = productFolderNames;
            this.outsideThePackage = outsideThePackage;
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Rebuilt on every call, so a local state folder that was out of reach earlier is tried
        /// again. The order is product folders first, then local state, then host sources.
        /// </summary>
        public IReadOnlyList<IssueReportLogSource> Enumerate()
        {
            var sources = new List<IssueReportLogSource>();

            foreach (var name in productFolderNames)
            {
                // The folder name also serves as the label for that source.
                sources.Add(new IssueReportLogSource(MSEnvironment.GetLogsDirectory(name), name));
            }

            var localStatePath = TryGetLocalStatePath();
            if (localStatePath is not null)
            {
                // The label is the relative path LocalState\Logs rather than the full local path.
                sources.Add(new IssueReportLogSource(Path.Combine(localStatePath, "Logs"), Path.Combine("LocalState", "Logs")));
            }

            // Host sources are appended unchanged and never deduplicated against the product
            // folders.
            sources.AddRange(outsideThePackage);

            return sources;
        }

        private string TryGetLocalStatePath()
        {
            try
            {
                // Yields null both when there is no local folder and, through the catch, when
                // reaching it throws.
                return EldaNixData.Current.LocalFolder?.Path;
            }
            catch (Exception ex)
            {
                // The report goes on without the local state logs.
                logger.LogWarn("The package's local state folder is out of reach.", ex);
                return null;
            }
        }
    }
}
