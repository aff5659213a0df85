/*
 * Immutable event data pairing a package id with separate download and installation progress
 * values, which are set once in the constructor and stored unchecked.
 */
using System;

namespace QuareFen.Packages
{
    public class ExternalPackageInstallationProgressEventArgs : EventArgs
    {
        public ExternalPackageInstallationProgressEventArgs(string packageId, double downloadProgress, double installationProgress)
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
