/*
 * Carries a package id with its download and installation progress values, all fixed at
 * construction, for reporting an external package install through an event.
 */
using System;

namespace QuareFen.Windows.Packages
{
    public class ExternalPackageInstallationProgressEventArgs : EventArgs
    {
        public ExternalPackageInstallationProgressEventArgs(string packageId,  double downloadProgress, double installationProgress)
        {
            PackageId = packageId;
            DownloadProgress = downloadProgress;
            InstallationProgress = installationProgress;
        }

        public string PackageId { get; }

        public double DownloadProgress { get; }

        public double InstallationProgress { get; }

    }
}
